-- The tables of EETCli, for PostgreSQL (the stand-in for SQL Anywhere).
CREATE SCHEMA dba;

CREATE TABLE dba.cis00eet_zadost (
    uuid uuid PRIMARY KEY,
    dat_odesl timestamp NOT NULL,
    prvni_zaslani boolean NOT NULL,
    overeni boolean NOT NULL,
    dic_popl varchar(12) NOT NULL,
    dic_poverujiciho varchar(12),
    id_provoz integer NOT NULL,
    id_pokl varchar(20) NOT NULL,
    porad_cis varchar(25) NOT NULL,
    dat_trzby timestamp NOT NULL,
    celk_trzba numeric(12, 2) NOT NULL,
    zakl_nepodl_dph numeric(12, 2),
    zakl_dan1 numeric(12, 2),
    dan1 numeric(12, 2),
    zakl_dan2 numeric(12, 2),
    dan2 numeric(12, 2),
    zakl_dan3 numeric(12, 2),
    dan3 numeric(12, 2),
    cest_sluz numeric(12, 2),
    pouzit_zboz1 numeric(12, 2),
    pouzit_zboz2 numeric(12, 2),
    pouzit_zboz3 numeric(12, 2),
    urceno_cerp_zuct numeric(12, 2),
    cerp_zuct numeric(12, 2),
    blokace boolean NOT NULL,
    bkp varchar(44)
);

CREATE TABLE dba.cis00eet_potvrzeni (
    uuid uuid NOT NULL REFERENCES dba.cis00eet_zadost,
    dat_prij timestamp NOT NULL,
    fik varchar(39) NOT NULL
);

CREATE TABLE dba.cis00eet_varovani (
    uuid uuid NOT NULL REFERENCES dba.cis00eet_zadost,
    kod_varov integer NOT NULL,
    varovani text
);

CREATE TABLE dba.cis00eet_chyba (
    uuid uuid NOT NULL REFERENCES dba.cis00eet_zadost,
    dat_odmit timestamp NOT NULL,
    kod integer NOT NULL,
    chyba text,
    pkp text
);
