#!/usr/bin/env bash
# Prepara la base de datos del punto de venta: instala MariaDB de los paquetes de Debian si falta,
# la inicia, crea la base MIRILIX_System y el usuario sa con la clave que MainWindow escribe en
# Conexion.mirilix, y carga el esquema con sus datos iniciales. Se puede correr mas de una vez.
set -euo pipefail
aqui=$(cd "$(dirname "$0")" && pwd)

if ! command -v mariadb >/dev/null || ! [ -x /usr/sbin/mariadbd ]; then
  export DEBIAN_FRONTEND=noninteractive
  apt-get update -qq
  apt-get install -y -qq mariadb-server >/dev/null
fi

if ! mariadb-admin ping --silent 2>/dev/null; then
  service mariadb start >/dev/null 2>&1 || {
    mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
    (mysqld_safe >/dev/null 2>&1 &)
  }
  for _ in $(seq 60); do mariadb-admin ping --silent 2>/dev/null && break; sleep 1; done
fi

mariadb -u root <<'SQL'
CREATE DATABASE IF NOT EXISTS MIRILIX_System CHARACTER SET utf8mb4 COLLATE utf8mb4_unicode_ci;
CREATE USER IF NOT EXISTS 'sa'@'localhost' IDENTIFIED BY '<DB_PASSWORD>';
CREATE USER IF NOT EXISTS 'sa'@'127.0.0.1' IDENTIFIED BY '<DB_PASSWORD>';
GRANT ALL PRIVILEGES ON *.* TO 'sa'@'localhost';
GRANT ALL PRIVILEGES ON *.* TO 'sa'@'127.0.0.1';
SQL
mariadb -u root MIRILIX_System < "$aqui/MIRILIX_System.sql"
echo "Base de datos MIRILIX_System lista."
